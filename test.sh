#!/bin/bash
cd "$(dirname "$0")"
U=http://127.0.0.1:8390/upload.aspx D=site/Home/upfiles/test T=tests/300x200.png pass=0 fail=0
rm -rf $D; mkdir -p $D; printf 'one\r\ntwo\n' > $D.txt
./start.sh 8390 & pid=$!
trap 'kill $pid; wait $pid' EXIT
for i in $(seq 90); do curl -sf -m 60 $U > /dev/null && break; sleep 1; done
post() { R=$(curl -s $U -F path=Home.upfiles.test -F ext=txt,png -F size=${SIZE:-1048576} "$@"); L1=${R%%$'\n'*}; L2=${R:${#L1}+1}; }
check() { if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1: $R"; fi; }
size() { file -b "site${1:-$L1}" | awk -F', ' '{print $2}'; }

post -F f=@$D.txt
check "by form name" '[[ $L1 =~ ^/Home/upfiles/test/[0-9a-f]{32}\.txt$ && -z $L2 ]] && cmp -s site$L1 $D.txt'
n=$(ls $D | wc -l); post -F "f=@$D.txt;filename=a.exe" -F f_old=/k.txt
check "extension refused" '[[ $L1 == /k.txt && -n $L2 && $(ls $D | wc -l) == $n ]]'
SIZE=3 post -F f=@$D.txt -F f_old=/k.txt
check "size refused" '[[ $L1 == /k.txt && -n $L2 && $(ls $D | wc -l) == $n ]]'
post -F f_old=/Home/upfiles/news/a.txt
check "old kept" '[[ $L1 == /Home/upfiles/news/a.txt && -z $L2 ]]'
post -F f_old=$'/a\r\n.txt'
check "line breaks" '[[ $L1 == /a.txt ]]'
post -F required=1
check "required" '[[ -n $L2 ]]'
post -F f=@$T -F save=photo
check "save name" '[[ $L1 == /Home/upfiles/test/photo.png ]]'

post -F f=@$T -F f_cut=30,20,120,80,60,40
check "crop" '[[ $(size) == "60 x 40" ]]'
post -F f=@$T -F f_cut=1,2
check "no region" 'cmp -s site$L1 $T'; old=$L1
cp $T $D.png; post -F f_old=${D#site}.png -F f_cut=0,0,9,9,9,9
check "outside folder" 'cmp -s $D.png $T'
post -F f=@$T -F w=100 -F h=100 -F type=EqualProportion
check "EqualProportion" '[[ $(size) =~ ^"100 x 6"[67]$ ]]'
post -F f=@$T -F w=100 -F h=100 -F type=Cut
check "Cut" '[[ $(size) == "100 x 100" ]]'
post -F f=@$T -F w=100 -F h=
check "width alone" '[[ $(size) == "100 x"* ]]'
post -F f=@$T -F w=400 -F h=300
check "small picture" 'cmp -s site$L1 $T && [[ -z $L2 ]]'
post -F f=@$D.txt -F w=100
check "text with width" 'cmp -s site$L1 $D.txt && [[ -z $L2 ]]'
post -F f=@$T -F w=100 -F logo=1; a=$L1; post -F f=@$T -F w=100 -F logo=0
check "logo" '[[ $(size $a) == $(size) ]] && ! cmp -s site$a site$L1'
post -F f_old=$old -F w=100
check "old too big" '[[ $L1 != $old && $(size) == "100 x"* && $(size $old) == "300 x 200" ]]'

echo "$pass passed, $fail failed"
[ $fail = 0 ]
